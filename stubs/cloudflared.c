/* Stand-in for the tunnel program cloudflared, for runs and tests here. It is a native executable
 * so that Process.GetProcessesByName("cloudflared") finds it. It opens no tunnel:
 *   service install <token>  leaves a process of it running in the background as the tunnel
 *                            (its command line holds the token);
 *   service uninstall        ends the running tunnel processes.
 * stubs/run.sh builds it; the download stand-in serves it as the installer. */
#include <dirent.h>
#include <fcntl.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc == 4 && !strcmp(argv[1], "service") && !strcmp(argv[2], "install")) {
        pid_t pid = fork();
        if (pid < 0) { perror("fork"); return 1; }
        if (pid == 0) {
            int nul = open("/dev/null", O_RDWR);
            setsid();
            dup2(nul, 0); dup2(nul, 1); dup2(nul, 2);
            for (;;) pause();
        }
        printf("Tunnel service installed and started (pid %d).\n", (int)pid);
        return 0;
    }
    if (argc == 3 && !strcmp(argv[1], "service") && !strcmp(argv[2], "uninstall")) {
        char self[32], comm[64], path[64];
        int ended = 0;
        snprintf(self, sizeof self, "%d", (int)getpid());
        DIR *proc = opendir("/proc");
        for (struct dirent *e; proc && (e = readdir(proc));) {
            if (e->d_name[0] < '1' || e->d_name[0] > '9' || !strcmp(e->d_name, self)) continue;
            snprintf(path, sizeof path, "/proc/%s/comm", e->d_name);
            FILE *f = fopen(path, "r");
            if (!f) continue;
            if (fgets(comm, sizeof comm, f) && !strcmp(comm, "cloudflared.exe\n") && kill(atoi(e->d_name), SIGTERM) == 0) ended++;
            fclose(f);
        }
        if (proc) closedir(proc);
        if (ended) printf("Tunnel service uninstalled (%d process ended).\n", ended);
        else printf("Cannot remove service: the service does not exist.\n");
        return 0;
    }
    fprintf(stderr, "usage: cloudflared.exe service install <token> | service uninstall\n");
    return 1;
}
