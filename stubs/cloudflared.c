/* Stand-in for the tunnel program cloudflared, for runs and tests here. It is a native executable
 * so that Process.GetProcessesByName("cloudflared") finds it. It opens no tunnel:
 *   service install <token>  leaves "tunnel run --token <token>" running in the background;
 *   tunnel run --token <t>   is the tunnel: it waits until it is ended;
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
        char self[4096] = "";
        if (readlink("/proc/self/exe", self, sizeof self - 1) < 0) { perror("readlink"); return 1; }
        pid_t pid = fork();
        if (pid < 0) { perror("fork"); return 1; }
        if (pid == 0) {
            /* the service host: a shell that waits for the tunnel, so that an ended tunnel is
             * reaped at once and no longer listed among the processes */
            int nul = open("/dev/null", O_RDWR);
            setsid();
            dup2(nul, 0); dup2(nul, 1); dup2(nul, 2);
            execl("/bin/sh", "sh", "-c", "\"$0\" tunnel run --token \"$1\" & wait", self, argv[3], (char *)NULL);
            _exit(127);
        }
        printf("Tunnel service installed and started.\n");
        return 0;
    }
    if (argc == 5 && !strcmp(argv[1], "tunnel") && !strcmp(argv[2], "run") && !strcmp(argv[3], "--token")) {
        for (;;) pause();
    }
    if (argc == 3 && !strcmp(argv[1], "service") && !strcmp(argv[2], "uninstall")) {
        char self[32], comm[64], path[300];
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
